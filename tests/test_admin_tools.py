"""管理工具：成绩统计与导出、系统设置、备份与还原、登录日志、在线用户。"""
import datetime
import html
import io
import os
import re
import sqlite3
import zipfile

import pytest

from conftest import hidden_fields, post_form

TODAY = datetime.date.today().strftime('%Y-%m-%d')
MD5_123 = '202cb962ac59075b964b07152d234b70'  # 密码 123


def text(r):
    """页面去掉标签后的可见文字。"""
    return ' '.join(html.unescape(re.sub(r'<[^>]+>', ' ', r.text)).split())


def add_user(site, user_id, user_no, name, office=1, kind=1, power=2):
    con = site.db()
    con.execute("INSERT INTO TestUser(UserID,UserNO,UserName,UserPSW,UserPower,OfficeID,UserKindID,DutyID) "
                "VALUES(?,?,?,?,?,?,?,1)", (user_id, user_no, name, MD5_123, power, office, kind))
    con.commit()
    con.close()


def alert(r):
    m = re.search(r"alert\('([^']*)'", r.text)
    return m.group(1) if m else ''


# ---------- 成绩统计 ----------

def arrange_exam_results(site):
    add_user(site, 11, 'tj001', '张统计', office=1)
    add_user(site, 12, 'tj002', '李统计', office=2, kind=2)
    con = site.db()
    con.execute("INSERT INTO Office(OfficeID,Office,SortID) VALUES(2,'内科',1)")
    con.execute("INSERT INTO UserKind(UserKindID,UserKind,SortID) VALUES(2,'护士',1)")
    con.execute("INSERT INTO ExamLog(ExamLogID,ExamName,TestNum,Score,ExamStartTime,ExamEndTime,AddUserID) "
                "VALUES(1,'内科月考',10,100,?,?,1)", (TODAY + ' 08:00:00', TODAY + ' 23:00:00'))
    for rid, uid, score, end in ((1, 11, 80, '09:30:00'), (2, 11, 90, '10:30:00'), (3, 12, 70, '')):
        con.execute("INSERT INTO ExamReplyLog(ExamReplyLogID,ExamLogID,UserID,ReplyStartTime,ReplyEndTime,UserScore) "
                    "VALUES(?,1,?,?,?,?)", (rid, uid, TODAY + ' 09:00:00', TODAY + ' ' + end if end else '', score))
    # 一名考生尚未开考（ReplyStartTime 为空），不计入
    con.execute("INSERT INTO ExamReplyLog(ExamReplyLogID,ExamLogID,UserID,UserScore) VALUES(4,1,1,0)")
    # 随机命题考试：总分来自 RandExamRange（10 题 x 2 分）
    con.execute("INSERT INTO RandExamLog(RandExamLogID,ExamName,ExamStartTime,ExamEndTime,AddUserID) "
                "VALUES(1,'随机抽考',?,?,1)", (TODAY + ' 08:00:00', TODAY + ' 23:00:00'))
    con.execute("INSERT INTO RandExamRange(RandExamLogID,Styleid,TestNum,TKID,Score) VALUES(1,1,10,1,2)")
    con.execute("INSERT INTO RandExamReplyLog(RandExamLogID,UserID,ReplyStartTime,ReplyEndTime,UserScore) "
                "VALUES(1,12,?,?,15)", (TODAY + ' 11:00:00', TODAY + ' 11:20:00'))
    con.commit()
    con.close()


def stat_values(**kw):
    v = {'tbxStartTime': TODAY, 'tbxEndTime': TODAY, 'rdBtnlExam': '1'}
    v.update(kw)
    return v


@pytest.fixture(scope='module')
def exam_results(site):
    arrange_exam_results(site)


def test_statistics_show_results_and_export(site, exam_results):
    s, _ = site.login()
    url = site.url('Admin_Statistics.aspx')
    r = post_form(s, url, stat_values(), 'btnSearch')
    t = text(r)
    assert '张统计' in t and '李统计' in t and '内科月考' in t
    # 每位考生一行平均成绩：张 (80+90)/2，李 70；未开考的管理员不出现
    assert re.findall(r'平均成绩：([\d.]+)', t) == ['85.0', '70.0']
    assert '未交卷' in t and '管理员' not in t.split('成绩 ', 1)[1]

    # 按科室筛选
    r = post_form(s, url, stat_values(ddlOffice='2'), 'btnSearch')
    assert '李统计' in text(r) and '张统计' not in text(r)

    # 随机命题考试：总分 = 10 x 2
    r = post_form(s, url, stat_values(rdBtnlExam='2'), 'btnSearch')
    t = text(r)
    assert '随机抽考' in t and ' 20 15 ' in t + ' '

    # Excel 导出：真正的 .xls（OLE2），含考生与成绩
    r = post_form(s, url, stat_values(tbxUserNo='tj002'), 'btnExcel')
    assert r.content[:4] == b'\xd0\xcf\x11\xe0'
    assert '李统计'.encode('utf-16-le') in r.content and '内科月考'.encode('utf-16-le') in r.content
    assert b'70' in r.content
    assert 'Statistics_user.xls' in r.headers.get('Content-Disposition', '')

    # TXT 导出
    r = post_form(s, url, stat_values(), 'btnexpr')
    body = r.content.decode('utf-8')
    assert body.startswith('编号\t考生') and '张统计' in body and '平均成绩：85.0' in body


def test_statistics_avg_by_office_and_kind(site, exam_results):
    s, _ = site.login()
    url = site.url('Admin_Statistics_Avg.aspx')
    r = post_form(s, url, stat_values(), 'btnSearch')
    t = text(r)
    # 科室 x 用户类别：默认科室/管理员 = 张 (80, 90)，内科/护士 = 李 70
    assert re.search(r'默认科室 管理员 [\d: -]+至[\d: -]+ 85(\.0)?\b', t)
    assert re.search(r'内科 护士 [\d: -]+至[\d: -]+ 70(\.0)?\b', t)
    r = post_form(s, url, stat_values(), 'btnExcel')
    assert r.content[:4] == b'\xd0\xcf\x11\xe0' and '内科'.encode('utf-16-le') in r.content
    r = post_form(s, url, stat_values(), 'btnexpr')
    assert '护士' in r.content.decode('utf-8')
    # 未填日期：提示
    r = post_form(s, url, stat_values(tbxStartTime=''), 'btnSearch')
    assert alert(r) == '请设置日期'


def test_statistics_exports_every_exam_in_its_column_and_keeps_the_filter(site, exam_results):
    s, _ = site.login()
    url = site.url('Admin_Statistics.aspx')
    # 张统计有两次考试：其后李统计的考试行也要导出到 Excel
    r = post_form(s, url, stat_values(), 'btnExcel')
    assert '李统计'.encode('utf-16-le') in r.content and '平均成绩'.encode('utf-16-le') not in r.content
    # TXT：每次考试的试卷名、成绩都在表头的“试卷名”“成绩”列
    body = post_form(s, url, stat_values(), 'btnexpr').content.decode('utf-8')
    rows = [line.split('\t') for line in body.split('\r\n') if '内科月考' in line]
    assert [(row[2], row[8]) for row in rows] == [('内科月考', '80'), ('内科月考', '90'), ('内科月考', '70')]
    # 统计后页面仍选着所选科室，随后的导出按它筛选
    r = post_form(s, url, stat_values(ddlOffice='2'), 'btnSearch')
    body = post_form(s, url, {}, 'btnexpr', page=r).content.decode('utf-8')
    assert '李统计' in body and '张统计' not in body


def test_statistics_leave_out_the_day_before_the_start(site, exam_results):
    yesterday = (datetime.date.today() - datetime.timedelta(days=1)).strftime('%Y-%m-%d')
    add_user(site, 13, 'tj003', '王昨日', office=1)
    con = site.db()
    con.execute("INSERT INTO ExamReplyLog(ExamReplyLogID,ExamLogID,UserID,ReplyStartTime,ReplyEndTime,UserScore) "
                "VALUES(5,1,13,?,?,40)", (yesterday + ' 09:00:00', yesterday + ' 09:30:00'))
    con.commit()
    con.close()
    s, _ = site.login()
    r = post_form(s, site.url('Admin_Statistics.aspx'), stat_values(), 'btnSearch')
    assert '王昨日' not in text(r)
    r = post_form(s, site.url('Admin_Statistics.aspx'), stat_values(tbxStartTime=yesterday), 'btnSearch')
    assert '王昨日' in text(r)
    # 平均分：今天只有张 (80, 90)
    r = post_form(s, site.url('Admin_Statistics_Avg.aspx'), stat_values(), 'btnSearch')
    assert re.search(r'默认科室 管理员 %s 00:00:00 至[\d: -]+ 85(\.0)?\b' % TODAY, text(r))


# ---------- 系统设置 ----------

def test_setting_saved_read_back_and_index_asks_login(site):
    s, _ = site.login()
    url = site.url('Admin_UserSetting.aspx')
    r = post_form(s, url, {'rblIsTrainTestNeedLogin': 'TRUE'}, 'btnOK')
    assert alert(r) == '数据保存成功'
    con = site.db()
    assert con.execute('SELECT IsTrainTestNeedLogin FROM UserSetting').fetchone()[0] == 'TRUE'
    con.close()
    r = s.get(url)
    assert hidden_fields(r.text)['rblIsTrainTestNeedLogin'] == 'TRUE'
    # 未登录的访客打开首页被送去登录
    r = site.session().get(site.url('index.aspx'), allow_redirects=False)
    assert 'Login.aspx' in r.headers.get('Location', '') + r.text
    # 改回不需要登录：访客看到首页
    post_form(s, url, {'rblIsTrainTestNeedLogin': 'FALSE'}, 'btnOK')
    r = site.session().get(site.url('index.aspx'), allow_redirects=False)
    assert r.status_code == 200 and 'Login.aspx' not in r.headers.get('Location', '')

    r = post_form(s, url, {'rblShowTestAnser': 'FALSE'}, 'btnAnserOK')
    assert '数据保存成功' in text(r)
    con = site.db()
    assert con.execute('SELECT ShowTestAnswer FROM UserSetting').fetchone()[0] == 'FALSE'
    con.close()


def test_setting_background_image_upload(site):
    s, _ = site.login()
    url = site.url('Admin_UserSetting.aspx')
    png = b'\x89PNG\r\n\x1a\n' + b'test-image'
    r = post_form(s, url, {}, 'btnBrowse', files={'FileUpload1': ('bg.png', png, 'image/png')})
    assert alert(r) == '设置成功!'
    with open(site.path + '/image/userlogin-background-image.gif', 'rb') as f:
        assert f.read() == png
    # 首页框中的登录框与 Login.aspx 以它为背景
    box = re.search(r'<iframe src="([^"]*)"', site.session().get(site.url('index.aspx')).text).group(1)
    for page in (box, 'Login.aspx'):
        bg = re.search(r'background-image:url\(([^)]*)\)', site.session().get(site.url(page)).text).group(1)
        assert site.session().get(site.url(bg)).content == png
    r = post_form(s, url, {}, 'btnBrowse', files={'FileUpload1': ('bg.txt', b'x', 'text/plain')})
    assert '文件类型有误' in alert(r)
    with open(site.path + '/image/userlogin-background-image.gif', 'rb') as f:
        assert f.read() == png
    # 恢复默认图片
    r = post_form(s, url, {}, 'btnBackOld')
    assert alert(r) == '设置成功!'
    with open(site.path + '/image/userlogin-background-image.gif', 'rb') as f:
        assert f.read().startswith(b'GIF')


def test_setting_practice_open_percent_marks_questions(site):
    bank = site.db('TKdb/YXJC.dll')
    for i in range(1, 11):
        bank.execute("INSERT INTO AllTest(AllTestid,TableName,TableID,StyleID,IsFav) "
                     "VALUES(?, 'ATEST', ?, ?, 'FALSE')", (i, i, 1 if i <= 6 else 2))
    bank.commit()
    bank.close()
    # 第二个题库的文件不存在：跳过，不报错
    con = site.db()
    con.execute("INSERT INTO TK(TKID,TKName,AppEName) VALUES(2,'缺文件题库','NOFILE')")
    con.commit()
    con.close()
    s, _ = site.login()
    r = post_form(s, site.url('Admin_UserSetting.aspx'), {'tbxEP': '50'}, 'btnEP')
    assert alert(r) == '题库练习开放百分比设置完成！'
    bank = site.db('TKdb/YXJC.dll')
    counts = dict(bank.execute("SELECT StyleID, sum(IsFav='FALSE') FROM AllTest GROUP BY StyleID"))
    total = bank.execute("SELECT count(*) FROM AllTest WHERE IsFav='TRUE'").fetchone()[0]
    bank.close()
    assert counts == {1: 3, 2: 2} and total == 5
    con = site.db()
    assert con.execute('SELECT TKOpenPercent FROM UserSetting').fetchone()[0] in ('50', 50)
    con.execute('DELETE FROM TK WHERE TKID=2')
    con.commit()
    con.close()
    r = site.session().get(site.url('Admin_UserSetting.aspx'))
    assert 'tbxEP' not in r.text  # 未登录看不到设置
    r = s.get(site.url('Admin_UserSetting.aspx'))
    assert hidden_fields(r.text)['tbxEP'] == '50'


# ---------- 备份与还原 ----------

def user_exists(site, user_no):
    con = site.db()
    n = con.execute('SELECT count(*) FROM TestUser WHERE UserNO=?', (user_no,)).fetchone()[0]
    con.close()
    return n == 1


def delete_user(site, user_no):
    con = site.db()
    con.execute('DELETE FROM TestUser WHERE UserNO=?', (user_no,))
    con.commit()
    con.close()


def test_backup_zip_holds_databases_and_restore_brings_back_user(site):
    add_user(site, 21, 'bf001', '王备份')
    for sub, name in (('ExamMaindb', 'ExamLogTest_7.db'), ('ExamLog', 'ExamLog_7.db')):
        with open('%s/%s/%s' % (site.path, sub, name), 'wb') as f:
            f.write(b'exam-data-' + sub.encode())
    s, _ = site.login()
    url = site.url('Admin_DbBackup.aspx')
    r = post_form(s, url, {}, 'btnAll')
    z = zipfile.ZipFile(io.BytesIO(r.content))
    names = set(z.namelist())
    assert {'DbBackup/Userdb/Userdb.db', 'DbBackup/ExamMaindb/ExamLogTest_7.db',
            'DbBackup/ExamLog/ExamLog_7.db'} <= names
    assert z.read('DbBackup/ExamLog/ExamLog_7.db') == b'exam-data-ExamLog'
    backup = r.content
    userdb = z.read('DbBackup/Userdb/Userdb.db')

    # 删除用户与考试文件后，从备份还原
    delete_user(site, 'bf001')
    os.remove(site.path + '/ExamLog/ExamLog_7.db')
    os.remove(site.path + '/ExamMaindb/ExamLogTest_7.db')
    # 未登录的访问者不能还原
    r = post_form(site.session(), url, {}, 'btnReAll', page=s.get(url), files={'fileAll': ('DbBackup.zip', backup, 'application/zip')})
    assert 'Admin_Login.aspx' in r.text and not user_exists(site, 'bf001')
    r = post_form(s, url, {}, 'btnReAll', files={'fileAll': ('DbBackup.zip', backup, 'application/zip')})
    assert '还原成功' in r.text, text(r)[-500:]
    assert user_exists(site, 'bf001')
    with open(site.path + '/ExamLog/ExamLog_7.db', 'rb') as f:
        assert f.read() == b'exam-data-ExamLog'
    assert os.path.exists(site.path + '/ExamMaindb/ExamLogTest_7.db')
    assert not os.path.exists(site.path + '/DbBackup')

    # 导入旧用户库（Admin_InputOldDB）：旧版只有用户、科室、职称、类别与设置几张表
    delete_user(site, 'bf001')
    old = old_userdb(site, userdb)
    url = site.url('Admin_InputOldDB.aspx')
    r = post_form(site.session(), url, {}, 'btnCover', page=s.get(url), files={'FileUpload2': ('old.db', old, 'application/octet-stream')})
    assert 'Admin_Login.aspx' in r.text and not user_exists(site, 'bf001')     # 未登录的访问者不能导入
    r = post_form(s, url, {}, 'btnCover', files={'FileUpload2': ('old.txt', old, 'text/plain')})
    assert '文件类型有误' in alert(r) and not user_exists(site, 'bf001')
    r = post_form(s, url, {}, 'btnCover', files={'FileUpload2': ('old.db', old, 'application/octet-stream')})
    assert alert(r) == '操作成功!'
    assert user_exists(site, 'bf001') and not os.path.exists(site.path + '/image/old.db')


def test_restore_fills_each_random_exam_range_from_its_bank(site):
    # 一条范围的题型已不在题库中，其后的范围仍要从题库取回题型与分数
    con = site.db()
    con.execute("INSERT INTO RandExamRange(RandExamRangeID,RandExamLogID,Styleid,TestNum,TKID) VALUES(51,9,99,1,1)")
    con.execute("INSERT INTO RandExamRange(RandExamRangeID,RandExamLogID,Styleid,TestNum,TKID) VALUES(52,9,5,1,1)")
    con.commit()
    con.close()
    s, _ = site.login()
    url = site.url('Admin_DbBackup.aspx')
    backup = post_form(s, url, {}, 'btnAll').content
    r = post_form(s, url, {}, 'btnReAll', files={'fileAll': ('DbBackup.zip', backup, 'application/zip')})
    assert '还原成功' in r.text
    con = site.db()
    row = con.execute('SELECT Style,Type,Score FROM RandExamRange WHERE RandExamRangeID=52').fetchone()
    con.close()
    assert row == ('简答题', 'JDTEST', 5.0)


def test_failed_restore_keeps_exam_files(site):
    # 旧版用户库缺少 AdminLogin 等表，导入回滚：不报还原成功，现有的考试记录文件不删
    s, _ = site.login()
    url = site.url('Admin_DbBackup.aspx')
    z = zipfile.ZipFile(io.BytesIO(post_form(s, url, {}, 'btnAll').content))
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, 'w') as out:
        out.writestr('DbBackup/Userdb/Userdb.db', old_userdb(site, z.read('DbBackup/Userdb/Userdb.db')))
    with open(site.path + '/ExamLog/ExamLog_8.db', 'wb') as f:
        f.write(b'exam-data-8')
    r = post_form(s, url, {}, 'btnReAll', files={'fileAll': ('DbBackup.zip', buf.getvalue(), 'application/zip')})
    assert '还原成功' not in r.text
    with open(site.path + '/ExamLog/ExamLog_8.db', 'rb') as f:
        assert f.read() == b'exam-data-8'


def old_userdb(site, userdb):
    """由备份中的 Userdb.db 做一个旧版用户库（小页面，上传体积小）。"""
    src = site.path + '/old-src.db'
    with open(src, 'wb') as f:
        f.write(userdb)
    dst = site.path + '/old-dst.db'
    con = sqlite3.connect(dst)
    con.execute('PRAGMA page_size=512')
    con.execute("ATTACH ? AS src", (src,))
    for t in ('Duty', 'Office', 'TestUser', 'UserKind', 'UserSetting'):
        sql = con.execute("SELECT sql FROM src.sqlite_master WHERE name=?", (t,)).fetchone()[0]
        con.execute(sql)
        con.execute('INSERT INTO %s SELECT * FROM src.%s' % (t, t))
    con.commit()
    con.execute('DETACH src')
    con.close()
    data = open(dst, 'rb').read()
    os.remove(src)
    os.remove(dst)
    return data


def test_user_test_db_backup_and_restore(site):
    con = site.db('UserTestdb/UserTestdb.db')
    con.execute("INSERT INTO Source(Srcid,Source,Sortid,Enabled,TKID,OldSrcid) VALUES(1,'用户来源',1,'TRUE',1,55)")
    con.commit()
    con.close()
    s, _ = site.login()
    url = site.url('Admin_UserTestDbBackup.aspx')
    r = post_form(s, url, {}, 'btnAll')
    z = zipfile.ZipFile(io.BytesIO(r.content))
    assert 'UserTestdb/UserTestdb.db' in z.namelist()
    r = post_form(s, url, {}, 'btnReAll', files={'fileAll': ('UserTestdb.zip', r.content, 'application/zip')})
    bank = site.db('TKdb/YXJC.dll')
    assert bank.execute('SELECT Source FROM Source WHERE Srcid=55').fetchone() == ('用户来源',)
    bank.close()


# ---------- 登录日志 ----------

def grid_rows(r):
    """gvList 的数据行（去掉标签的单元格文字）。"""
    table = re.search(r'<table[^>]*id="gvList".*?</table>', r.text, re.S).group(0)
    rows = re.findall(r'<tr[^>]*>(.*?)</tr>', table, re.S)[1:]
    return [[html.unescape(re.sub(r'<[^>]+>', '', c)).strip() for c in re.findall(r'<td[^>]*>(.*?)</td>', row, re.S)]
            for row in rows]


def test_login_log_counts_sign_ins(site):
    add_user(site, 31, 'll001', '赵日志')
    site.login('ll001', '123')
    site.login('ll001', '123')
    con = site.db()
    con.execute("INSERT INTO AdminLogin(UserID,LoginTime,OnTime) VALUES(31,'2020-01-01 08:00:00',30)")
    con.commit()
    con.close()
    s, _ = site.login()
    url = site.url('Admin_LoginLog.aspx')
    # 全部记录：三次登录，在线 30 分钟
    r = post_form(s, url, {'txbUserNO': 'll001'}, 'btnSearch')
    row = grid_rows(r)[0]
    assert row[1:3] == ['ll001', '赵日志'] and row[7:9] == ['30', '3']
    # 今天：两次登录
    r = post_form(s, url, {'txbUserNO': 'll001', 'tbxBeginTime': TODAY, 'tbxEndTime': TODAY}, 'btnSearch')
    assert grid_rows(r)[0][8] == '2'
    # 导出 TXT
    e = post_form(s, url, {}, 'btnexpr', page=r)
    assert 'll001\t\t赵日志' in e.content.decode('utf-8')
    # 查看个人登录记录
    p = post_form(s, url, {}, None, page=r, event_target='gvList$ctl02$LinkButton1')
    assert len(grid_rows(p)) == 2 and TODAY in text(p)
    p = s.get(site.url('Admin_LoginLog_Person.aspx?UserID=31&BeginTime=&EndTime='))
    assert len(grid_rows(p)) == 3
    # 删除 2021 年以前的记录
    r = post_form(s, url, {'tbxTimeDel': '2021-01-01'}, 'btnBatchDel')
    assert alert(r) == '删除成功。'
    con = site.db()
    assert [t[:10] for (t,) in con.execute('SELECT LoginTime FROM AdminLogin WHERE UserID=31')] == [TODAY, TODAY]
    con.close()
    # 无条件查询：提示
    r = post_form(s, url, {}, 'btnSearch')
    assert alert(r) == '请至少设置一个查询条件'


def test_login_log_second_page(site):
    con = site.db()
    for i in range(22):
        con.execute("INSERT INTO TestUser(UserID,UserNO,UserName) VALUES(?,?,?)", (100 + i, 'pg%03d' % i, '翻页%d' % i))
        con.execute("INSERT INTO AdminLogin(UserID,LoginTime,OnTime) VALUES(?,'2019-05-05 08:00:00',5)", (100 + i,))
    con.commit()
    con.close()
    s, _ = site.login()
    r = post_form(s, site.url('Admin_LoginLog.aspx'), {'tbxBeginTime': '2019-05-01', 'tbxEndTime': '2019-05-31'}, 'btnSearch')
    assert len(grid_rows(r)) == 20
    link = html.unescape(re.search(r'<a href="([^"]*page=2)"', r.text).group(1))
    r = s.get(site.url(link))
    rows = grid_rows(r)
    assert len(rows) == 2 and rows[0][0] == '21' and rows[0][7:9] == ['5', '1']


# ---------- 在线用户 ----------

def online_users(r):
    return re.findall(r"Action=Del&UserID=(\d+)", r.text)


def test_user_online_lists_and_signs_out(site):
    add_user(site, 41, 'on001', '钱在线')
    add_user(site, 42, 'on002', '孙在线')
    site.login('on001', '123')
    site.login('on002', '123')
    s, _ = site.login()
    url = site.url('UserOnline.aspx')
    r = s.get(url)
    assert {'41', '42', '1'} <= set(online_users(r)) and '钱在线' in text(r)
    # 注销一个用户
    r = s.get(url + '?Action=Del&UserID=41')
    assert '41' not in online_users(r) and '42' in online_users(r)
    con = site.db()
    assert con.execute('SELECT IsOnline FROM TestUser WHERE UserID=41').fetchone()[0] == 'FALSE'
    con.close()
    # 按条件查询
    r = post_form(s, url, {'txbUserNO': 'on00'}, 'btnFind')
    assert '查询到1条符合条件的数据' in text(r) and online_users(r) == ['42']
    # 注销勾选的用户
    r = post_form(s, url, {'cbbUserID_42': '42'}, 'btnCancelOnline', page=s.get(url))
    assert '42' not in online_users(r) and '1' in online_users(r)
    # 全部在线用户与导出
    r = post_form(s, url, {}, 'btnShowAll')
    assert '1' in online_users(r) and not {'41', '42'} & set(online_users(r))
    e = post_form(s, url, {}, 'btnexpr')
    assert '\tadmin\t管理员\t' in e.content.decode('utf-8') and '孙在线' not in e.content.decode('utf-8')


def test_heartbeat_keeps_a_user_online_and_silence_signs_him_off(site):
    add_user(site, 43, 'on003', '李心跳')
    s, _ = site.login('on003', '123')
    admin, _ = site.login()
    old = (datetime.datetime.now() - datetime.timedelta(minutes=10)).strftime('%Y-%m-%d %H:%M:%S')

    def set_refresh(value):
        con = site.db()
        con.execute('UPDATE TestUser SET RefreshTime=? WHERE UserID=43', (value,))
        con.commit()
        con.close()

    def is_online():
        con = site.db()
        v = con.execute('SELECT IsOnline FROM TestUser WHERE UserID=43').fetchone()[0]
        con.close()
        return v
    # 心跳页刷新在线时间，之后的过期清理不会把他注销
    for page in ('RefreshOutTime.aspx', 'IamOnline.aspx'):
        set_refresh(old)
        assert s.get(site.url(page)).status_code == 200
        admin.get(site.url('UserOnline.aspx'))
        assert is_online() == 'TRUE'
    # 超时未刷新的用户被清理为离线，在线人数随之变化
    set_refresh(old)
    r = admin.get(site.url('Menu.aspx?TKID=1&TKName=x'))
    assert is_online() == 'FALSE'
    count = int(re.search(r'在线人数:(\d+)', r.text).group(1))
    s.get(site.url('IamOnline.aspx'))
    r = admin.get(site.url('Menu.aspx?TKID=1&TKName=x'))
    assert int(re.search(r'在线人数:(\d+)', r.text).group(1)) == count + 1
