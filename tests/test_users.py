"""用户、用户类别、科室、职称：后台添加、列表、查询、锁定、导出、批量添加，
用户自己改密码，以及 XML 接口 ApiProccess。"""
import hashlib
import re
import urllib.parse

from conftest import hidden_fields, post_form

API = {'name': 'apiuser', 'password': 'API_PASSWORD_PLACEHOLDER'}


def alerts(r):
    return re.findall(r"alert\('([^']*)'\)", r.text)


def plain(r):
    return re.sub(r'\s+', ' ', re.sub(r'<[^>]+>', ' ', r.text))


def md5(s):
    return hashlib.md5(s.encode()).hexdigest()


def arrange_reference(site, kind, office, duty):
    """直接在 Userdb 中建一条用户类别、科室、职称，返回三者的 ID。"""
    con = site.db()
    ids = []
    for table, value in (('UserKind', kind), ('Office', office), ('Duty', duty)):
        cur = con.execute('INSERT INTO %s (%s, SortID) VALUES (?, 0)' % (table, table), (value,))
        ids.append(cur.lastrowid)
    con.commit()
    con.close()
    return ids


def user_row(site, user_no):
    con = site.db()
    row = con.execute('SELECT UserID, UserName, UserPSW, UserKindID, OfficeID, DutyID, IsLock, UserPower '
                      'FROM TestUser WHERE UserNO=?', (user_no,)).fetchall()
    con.close()
    return row


def add_user(s, site, values):
    form = {'txbUserName': '', 'tbxUserPSW': 'pw', 'rblUserPower': '2'}
    form.update(values)
    return post_form(s, site.url('Admin_User.aspx'), form, 'btnOK')


def assert_xls(content, texts):
    """OLE2/BIFF 文件头，且单元格文字在（HSSF 把非 ASCII 字符串存为 UTF-16LE，ASCII 存为单字节）。"""
    assert content[:8] == bytes.fromhex('D0CF11E0A1B11AE1')
    for t in texts:
        raw = t.encode('utf-16-le') if any(ord(c) > 127 for c in t) else t.encode()
        assert raw in content, t


def test_reference_data_added_listed_edited_exported(site):
    s, _ = site.login()
    for add, manage, field, name in (('Admin_UserKind.aspx', 'Admin_UserKind_Manage.aspx', 'tbxUserKind', '进修生'),
                                     ('Admin_Office.aspx', 'Admin_Office_Manage.aspx', 'tbxOffice', '心内科'),
                                     ('Admin_Duty.aspx', 'Admin_Duty_Manage.aspx', 'tbxDuty', '主管护师')):
        r = post_form(s, site.url(add), {field: name, 'tbxSortID': '3'}, 'btnOK')
        assert '添加成功！' in alerts(r)
        assert name in plain(s.get(site.url(manage)))
        # 同名再添加：页面的拒绝（唯一约束的错误），不多存一行
        r = post_form(s, site.url(add), {field: name, 'tbxSortID': '3'}, 'btnOK')
        assert '已经存在：%s，请不要重复添加！' % name in ''.join(alerts(r))
        con = site.db()
        assert con.execute('SELECT COUNT(*) FROM %s WHERE %s=?' % ((field[3:],) * 2), (name,)).fetchone()[0] == 1
        con.close()
    # 列表页的表格内改名，经 SqlDataSource 存入
    url = site.url('Admin_Duty_Manage.aspx')
    con = site.db()
    duty_id = con.execute("SELECT DutyID FROM Duty WHERE Duty='主管护师'").fetchone()[0]
    index = [r[0] for r in con.execute('SELECT DutyID FROM Duty ORDER BY SortID, DutyID')].index(duty_id)
    con.close()
    r = post_form(s, url, {}, event_target='grvDuty', event_argument='Edit$%d' % index)
    boxes = [k for k in hidden_fields(r.text) if k.startswith('grvDuty$')]
    update = re.search(r"__doPostBack\(&#39;(grvDuty\$ctl\d+\$ctl\d+)&#39;", r.text).group(1)
    r = post_form(s, url, {boxes[0]: '副主任护师', boxes[1]: '4'}, page=r, event_target=update)
    assert '副主任护师' in plain(r)
    con = site.db()
    assert con.execute('SELECT Duty, SortID FROM Duty WHERE DutyID=?', (duty_id,)).fetchone() == ('副主任护师', 4)
    con.close()
    # 表格内改为已有的名称：留在编辑状态并提示
    r = post_form(s, url, {}, event_target='grvDuty', event_argument='Edit$%d' % index)
    r = post_form(s, url, {boxes[0]: '默认职务', boxes[1]: '4'}, page=r, event_target=update)
    assert '此职称名称已经存在，请修改为别的名称！' in r.text
    con = site.db()
    assert con.execute('SELECT Duty FROM Duty WHERE DutyID=?', (duty_id,)).fetchone() == ('副主任护师',)
    con.close()
    r = post_form(s, site.url('Admin_Office_Manage.aspx'), {}, 'btnExcel_Out')
    assert_xls(r.content, ['科室', '默认科室', '心内科'])


def test_admin_adds_user_finds_and_locks_it(site):
    kind, office, duty = arrange_reference(site, '规培生', '外科', '住院医师')
    s, _ = site.login()
    r = add_user(s, site, {'txbUserNO': '5001', 'txbUserName': '刘一', 'tbxUserPSW': 'pw5001',
                           'ddlUserKind': str(kind), 'ddlOffice': str(office), 'ddlDuty': str(duty)})
    assert '操作成功完成！' in alerts(r)
    (uid, name, psw, k, o, d, lock, power), = user_row(site, '5001')
    assert (name, psw, k, o, d, lock, power) == ('刘一', md5('pw5001'), kind, office, duty, 'FALSE', 2)
    # 同一编号不能再添加
    r = add_user(s, site, {'txbUserNO': '5001', 'txbUserName': '刘二'})
    assert "已经存在编号='5001'" in r.text
    assert len(user_row(site, '5001')) == 1
    # 列表中有这一行；按姓名和科室查询只得到它
    listing = plain(s.get(site.url('Admin_User_Manage.aspx')))
    assert '5001 刘一 普通用户 住院医师 规培生 外科 否' in listing
    r = post_form(s, site.url('Admin_User_Manage.aspx'), {'txbUserName': '刘', 'ddlOffice': str(office)}, 'btnFind')
    assert '查询到1条符合条件的数据' in r.text and '刘一' in r.text
    # 勾选后锁定；被锁定的用户登录被拒
    r = post_form(s, site.url('Admin_User_Manage.aspx'), {'cbbUserID_%d' % uid: str(uid), 'rblOprate': '锁定'}, 'btnOK')
    assert '5001 刘一 普通用户 住院医师 规培生 外科 是' in plain(r)
    _, r = site.login('5001', 'pw5001')
    assert '您已被锁定' in r.text
    # 行内链接解锁后可登录
    s.get(site.url('Admin_User_Manage.aspx?Action=unlock&UserID=%d&page=1&' % uid))
    _, r = site.login('5001', 'pw5001')
    assert '您已被锁定' not in r.text and "location='User_Index.aspx'" in r.text


def test_user_delete_rules(site):
    s, _ = site.login()
    add_user(s, site, {'txbUserNO': '5101', 'txbUserName': '陈出题', 'rblUserPower': '3'})
    add_user(s, site, {'txbUserNO': '5102', 'txbUserName': '陈考生'})
    author = user_row(site, '5101')[0][0]
    examinee = user_row(site, '5102')[0][0]
    con = site.db()
    con.execute("INSERT INTO ExamLog (ExamName, AddUserID) VALUES ('出题人的试卷', ?)", (author,))
    con.commit()
    con.close()
    r = s.get(site.url('Admin_User_Manage.aspx?Action=del&UserID=1'))
    assert '不能删除自己。' in alerts(r)
    r = post_form(s, site.url('Admin_User_Manage.aspx'),
                  {'cbbUserID_%d' % author: str(author), 'cbbUserID_%d' % examinee: str(examinee), 'rblOprate': '删除'}, 'btnOK')
    assert '出题人的有试卷未删除不可以删除出题人' in r.text
    assert user_row(site, '5101') and not user_row(site, '5102') and user_row(site, 'admin')


def test_user_export_gives_xls_with_header_and_rows(site):
    s, _ = site.login()
    add_user(s, site, {'txbUserNO': '5201', 'txbUserName': '导出人', 'txbUserTel': '13800001111'})
    r = post_form(s, site.url('Admin_User_Manage.aspx'), {}, 'btnExcel')
    assert r.status_code == 200 and r.headers['Content-Type'] == 'application/octet-stream'
    assert_xls(r.content, ['编号', '用户名', '用户类别', '身份证号', 'admin', '5201', '导出人', '13800001111'])


def test_user_changes_password(site):
    s, _ = site.login()
    add_user(s, site, {'txbUserNO': '5301', 'txbUserName': '周改', 'tbxUserPSW': 'old1'})
    u, _ = site.login('5301', 'old1')
    url = site.url('User_AlterPSW.aspx')
    page = u.get(url, headers={'Referer': site.url('User_Left.aspx')})
    assert hidden_fields(page.text)['txbUserName'] == '周改'
    r = post_form(u, url, {'txbOldPSW': 'wrong', 'txbPSW': 'new1', 'txbPSW2': 'new1'}, 'btnOK', page=page)
    assert '原密码输入错误' in r.text
    r = post_form(u, url, {'txbOldPSW': 'old1', 'txbPSW': 'new1', 'txbPSW2': 'new2'}, 'btnOK', page=page)
    assert '两次密码输入不一致，请重新输入！' in alerts(r)
    assert user_row(site, '5301')[0][2] == md5('old1')
    r = post_form(u, url, {'txbOldPSW': 'old1', 'txbPSW': 'new1', 'txbPSW2': 'new1'}, 'btnOK', page=page)
    assert '密码修改成功！' in alerts(r)
    _, r = site.login('5301', 'new1')
    assert "location='User_Index.aspx'" in r.text
    _, r = site.login('5301', 'old1')
    assert '密码错误' in r.text


def test_password_restoration_page(site):
    s = site.session()
    r = s.get(site.url('PasswordRestoration.aspx'))
    assert 'tbxPSW1' not in r.text
    url = site.url('PasswordRestoration.aspx?pas=repassword')
    r = post_form(s, url, {'tbxUserName': 'nobody', 'tbxPSW1': 'x', 'tbxPSW2': 'x'}, 'btnOK')
    assert '本用户名不存在，请重新输入！' in alerts(r)
    r = post_form(s, url, {'tbxUserName': 'admin', 'tbxPSW1': 'admin', 'tbxPSW2': 'admin'}, 'btnOK')
    assert '修改密码成功！' in alerts(r)
    assert user_row(site, 'admin')[0][2] == md5('admin')


def test_batch_add_from_pasted_lines(site):
    kind, office, duty = arrange_reference(site, '实习生', '儿科', '护师')
    s, _ = site.login()
    lines = ['6001,吴一,p6001,2,女,1990-1-2,FALSE,123,某路1号,实习生,儿科,护师',
             '6002，吴二，p6002，3',
             '6003,吴三,p6003,9',
             '6004,吴四,p6004,2,男,,,,,,无此科室',
             '6005,吴五,p6005,2,未知',
             'admin,吴六,p6006,2']
    r = post_form(s, site.url('Admin_UserBatchAdd.aspx'), {'tbxData': '\r\n'.join(lines)}, 'btnOK')
    assert '2条数据录入成功,4条数据录入失败' in alerts(r)
    f = hidden_fields(r.text)
    assert '权限只能填写1,2,3,4,5,6' in f['tbxBad'] and '没有该科室的数据' in f['tbxBad'] and '性别只能填写男或女' in f['tbxBad']
    assert 'admin,吴六,p6006,2，原因：编号不能重复' in f['tbxBad']
    assert len(user_row(site, 'admin')) == 1
    _, r = site.login()
    assert "location='Admin_Index.aspx'" in r.text
    (_, name, psw, k, o, d, lock, power), = user_row(site, '6001')
    assert (name, psw, k, o, d, lock, power) == ('吴一', md5('p6001'), kind, office, duty, 'FALSE', 2)
    assert user_row(site, '6002')[0][7] == 3
    assert not user_row(site, '6003') and not user_row(site, '6004') and not user_row(site, '6005')


def test_api_answers_user_data(site):
    s = site.session()
    api = site.url('ApiProccess.aspx')
    r = s.get(api, params={'name': 'apiuser', 'password': 'bad', 'method': 'GetUserInfo', 'UserID': '1'})
    assert '<Error id="100">' in r.content.decode('gb2312')
    r = s.get(api, params=dict(API, method='GetUserInfo', UserID='1'))
    xml = r.content.decode('gb2312')
    assert xml.startswith('<?xml version="1.0" encoding="gb2312"?>')
    assert '<UserNO>admin</UserNO>' in xml and '<UserName>管理员</UserName>' in xml and '<Office>默认科室</Office>' in xml
    r = s.get(api, params=dict(API, method='GetUserInfo', UserID='x'))
    assert '<Error id="201">' in r.content.decode('gb2312')
    r = s.post(api, data=dict(API, method='AddUser', UserNO='7001', UserName='郑接口', UserPwd='p7001', Sex='男',
                              Office='默认科室', Duty='默认职务'))
    assert '添加用户成功！' in r.content.decode('gb2312')
    (uid, name, psw, k, o, d, lock, power), = user_row(site, '7001')
    assert (name, psw, o, d, power) == ('郑接口', md5('p7001'), 1, 1, 2)
    r = s.post(api, data=dict(API, method='AddUser', UserNO='7001', UserName='郑重复', UserPwd='p', Sex='男',
                              Office='默认科室', Duty='默认职务'))
    assert '添加用户失败！' in r.content.decode('gb2312') and len(user_row(site, '7001')) == 1
    csv = '工号,用户名,密码,性别,科室,职称\r\n7002,郑导入,p7002,女,默认科室,默认职务\r\n'.encode('gb2312')
    r = s.post(api, data=dict(API, method='ImportUsers'), files={'file': ('u.csv', csv)})
    assert '成功导入1条数据。' in r.content.decode('gb2312')
    assert user_row(site, '7002')[0][1] == '郑导入'
    r = s.get(api, params=dict(API, method='GetUserInfo', UserID=str(uid)))
    assert '<UserName>郑接口</UserName>' in r.content.decode('gb2312')


def test_api_adds_user_sent_in_gb2312(site):
    body = urllib.parse.urlencode(dict(API, method='AddUser', UserNO='7003', UserName='郑国标', UserPwd='p7003',
                                       Sex='男', Office='默认科室', Duty='默认职务'), encoding='gb2312')
    r = site.session().post(site.url('ApiProccess.aspx'), data=body,
                            headers={'Content-Type': 'application/x-www-form-urlencoded; charset=gb2312'})
    assert '添加用户成功！' in r.content.decode('gb2312')
    (_, name, _, _, o, d, _, _), = user_row(site, '7003')
    assert (name, o, d) == ('郑国标', 1, 1)


def test_excel_import_without_jet_fails_and_the_site_keeps_serving(site):
    # Linux 上没有 Jet：导入按原样报错，但 OleDbConnection 的终结器异常不能结束站点进程
    import time
    s, _ = site.login()
    r = post_form(s, site.url('Admin_UserKind.aspx'), {}, 'btnExcel_In', files={'fileup': ('k.xls', b'not excel')})
    assert r.status_code == 500 and 'OleDb' in r.text
    time.sleep(3)
    assert s.get(site.url('Admin_UserKind_Manage.aspx')).status_code == 200


def test_user_edit_saves_while_another_add_page_is_open(site):
    s, _ = site.login()
    add_user(s, site, {'txbUserNO': '5401', 'txbUserName': '孙原名'})
    uid = user_row(site, '5401')[0][0]
    url = site.url('Admin_User.aspx?Action=modi&UserID=%d' % uid)
    edit = s.get(url)
    s.get(site.url('Admin_User.aspx'))  # 另一窗口打开添加用户
    r = post_form(s, url, {'txbUserName': '孙新名', 'tbxUserPSW': ''}, 'btnOK', page=edit)
    assert '操作成功完成！' in alerts(r)
    assert user_row(site, '5401')[0][1] == '孙新名'


def test_user_add_with_an_impossible_birthday_is_refused(site):
    s, _ = site.login()
    r = add_user(s, site, {'txbUserNO': '5402', 'txbUserName': '孙生日', 'tbxYear': '1990', 'ddlMonth': '2', 'ddlDay': '30'})
    assert r.status_code == 200 and '出生日期无效' in alerts(r)
    assert not user_row(site, '5402')
