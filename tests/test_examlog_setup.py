"""统一命题（ExamLog）试卷的建立：Admin_ExamLog（添加/修改）、Admin_ExamLog_Manage（列表、查询、开放/结束、
复制、删除）、Admin_ExamLog_TestAdd（按题库/科目/章节/题型抽题，客户端回调）、Admin_ExamLog_Test（试题列表、删除、替换）、
Admin_ExamLog_TestInfo、Admin_ExamStyle（题型分值）、Admin_ExamLog_ShowAllTest（打印、导出 Word）。

make_exam() 经这些页面建立一份含两种题型的试卷，供其它测试模块导入使用。"""
import html
import os
import re

from conftest import post_form

ATEST, XTEST, PDTEST = 1, 4, 7  # 题库 YXJC 中的 StyleID：A1/A2型题、X型题、判断题
ATEST_KEY = 'ABCDEAB'            # 单选题 i 的答案为 ATEST_KEY[i-1]
PDTEST_KEY = 'BABABAB'           # 判断题 i 的答案（A 对、B 错）


def seed_bank(site):
    """在测试副本的题库文件中放入单选、多选、判断题各 7 道（章节 1000、科目 1、来源 1），只放一次。"""
    con = site.db('TKdb/YXJC.dll')
    if con.execute("SELECT COUNT(*) FROM ATest").fetchone()[0] == 0:
        for i in range(1, 8):
            con.execute("INSERT INTO ATest (ATestid, Maintitle, A, B, C, D, E, Answer, ItemNum) VALUES (?,?,?,?,?,?,?,?,5)",
                        (i, '单选题%d' % i, '甲', '乙', '丙', '丁', '戊', ATEST_KEY[i - 1]))
            con.execute("INSERT INTO XTest (XTestid, Maintitle, A, B, C, D, E, Answer, ItemNum) VALUES (?,?,?,?,?,?,?,?,5)",
                        (i, '多选题%d' % i, '子', '丑', '寅', '卯', '辰', 'AB'))
            con.execute("INSERT INTO PDTest (PDTestid, MainTitle, A, B, Answer) VALUES (?,?,?,?,?)",
                        (i, '判断题%d' % i, '对', '错', PDTEST_KEY[i - 1]))
            for table, style in (('ATEST', ATEST), ('XTEST', XTEST), ('PDTEST', PDTEST)):
                con.execute("INSERT INTO AllTest (TableName, TableID, StyleID, Cptid, Sbjid, SrcID) VALUES (?,?,?,1000,1,1)",
                            (table, i, style))
        con.commit()
    con.close()


def callback(s, url, page, arg):
    """模拟页面的客户端回调（ICallbackEventHandler），返回结果正文。"""
    from conftest import hidden_fields
    fields = hidden_fields(page.text)
    fields.update({'__CALLBACKID': '__Page', '__CALLBACKPARAM': arg})
    r = s.post(url, data=fields)
    assert r.status_code == 200, r.text[:2000]
    return r.text.split('|', 1)[1]


def add_exam(site, s, name, start='2020-01-01 08:00:00', end='2099-12-31 18:00:00', minutes='90', **extra):
    """经 Admin_ExamLog.aspx?Action=add 添加试卷，返回应答。"""
    url = site.url('Admin_ExamLog.aspx?Action=add&GoUrl=Admin_ExamLog.aspx')
    values = {'txbExamName': name, 'txbExamStartTime': start, 'txbExamEndTime': end, 'txbExamMinutes': minutes}
    values.update(extra)
    return post_form(s, url, values, 'btnOK')


def exam_id(site, name):
    con = site.db()
    row = con.execute("SELECT ExamLogID FROM ExamLog WHERE ExamName=?", (name,)).fetchone()
    con.close()
    return row and row[0]


def draw(site, s, examlogid, groups, url=None):
    """在抽题页按组（(StyleID, 题数) …，题库 1、科目 1、章节 1000）回调抽题，显示后全部加入试卷，返回最后的应答。"""
    url = url or site.url('Admin_ExamLog_TestAdd.aspx?ExamLogID=%d' % examlogid)
    page = s.get(url)
    arg = 'button' + ''.join('#1@1@1000@%d@%d@' % g for g in groups)
    assert callback(s, url, page, arg) == 'button_OK'
    shown = post_form(s, url, {}, 'btnCreatTest', page=page)
    return post_form(s, url, {}, 'btnAddAll', page=shown)


def make_exam(site, s, name, styles=(ATEST, PDTEST), **times):
    """经页面建立试卷并抽入两种题型各 5 道（试用版每次最多抽 5 道），返回 ExamLogID。s 为已登录的管理员会话。"""
    seed_bank(site)
    r = add_exam(site, s, name, **times)
    assert r.status_code == 200, r.text[:2000]
    examlogid = exam_id(site, name)
    assert examlogid, '试卷未建立'
    r = draw(site, s, examlogid, [(st, 5) for st in styles])
    assert '试题添加成功' in r.text, r.text[:2000]
    return examlogid


def paper(site, examlogid):
    return site.db('ExamMaindb/ExamLogTest_%d.db' % examlogid)


def exam_row(site, examlogid, cols='ExamName,TestNum,Score,IsExamEnd'):
    con = site.db()
    row = con.execute("SELECT %s FROM ExamLog WHERE ExamLogID=?" % cols, (examlogid,)).fetchone()
    con.close()
    return row


def alert(r):
    return re.findall(r"alert\('([^']*)'\)", r.text)


def test_add_exam_is_listed_with_its_paper_file(site):
    s, _ = site.login()
    r = add_exam(site, s, '内科出科考试', cbIsOpenScore='on', txbReadMe='闭卷')
    assert r.url.endswith('Admin_ExamLog_Manage.aspx')
    assert '内科出科考试' in r.text and '90分钟' in r.text
    examlogid = exam_id(site, '内科出科考试')
    con = site.db()
    row = con.execute("SELECT TKFileName,ExamStartTime,ExamEndTime,ExamMinutes,IsExamEnd,IsOpenScore,IsConfuse,AddUserID,ReadMe "
                      "FROM ExamLog WHERE ExamLogID=?", (examlogid,)).fetchone()
    admin = con.execute("SELECT UserID FROM TestUser WHERE UserNO='admin'").fetchone()[0]
    assert row == ('ExamLogTest_%d.db' % examlogid, '2020-01-01 08:00:00', '2099-12-31 18:00:00', 90,
                   'FALSE', 'TRUE', 'FALSE', admin, '闭卷')
    # 试卷数据库建在 ExamMaindb 目录中，其它页面都在那里找它（列表不显示“数据文件已损坏”）
    assert os.path.getsize(os.path.join(site.path, 'ExamMaindb', 'ExamLogTest_%d.db' % examlogid)) > 0
    assert '数据文件已损坏' not in r.text and 'Admin_ExamLog_Test.aspx?ExamLogID=%d' % examlogid in r.text


def test_draw_two_types_into_the_paper(site):
    s, _ = site.login()
    examlogid = make_exam(site, s, '两种题型试卷')
    r = s.get(site.url('Admin_ExamLog_Test.aspx?ExamLogID=%d' % examlogid))
    assert '两种题型试卷' in r.text
    assert len(re.findall(r'name="cbbAllTestid_\d+"', r.text)) == 10
    assert r.text.count('A1/A2型题') == 5 and r.text.count('判断题') >= 5
    assert '单选题' in r.text and 'Admin_ShowOneTest.aspx?AllTestid=' in r.text
    assert exam_row(site, examlogid, 'TestNum,Score') == (10, 10)
    con = paper(site, examlogid)
    assert sorted(con.execute("SELECT TableName,COUNT(*) FROM AllTest GROUP BY TableName").fetchall()) == [('ATEST', 5), ('PDTEST', 5)]
    assert con.execute("SELECT COUNT(*) FROM ATest").fetchone()[0] == 5
    con.close()
    r = s.get(site.url('Admin_ExamStyle.aspx?ExamLogID=%d' % examlogid))
    assert 'A1/A2型题' in r.text and '判断题' in r.text
    r = s.get(site.url('Admin_ExamLog_TestInfo.aspx?ExamLogID=%d' % examlogid))
    assert re.search(r'合计</td><td[^>]*>10</td><td[^>]*>10</td>', r.text)


def test_draw_callbacks_cascade_and_skip_questions_already_in_the_paper(site):
    s, _ = site.login()
    seed_bank(site)
    add_exam(site, s, '回调试卷')
    examlogid = exam_id(site, '回调试卷')
    url = site.url('Admin_ExamLog_TestAdd.aspx?ExamLogID=%d' % examlogid)
    page = s.get(url)
    assert callback(s, url, page, 'TKClass#1') == 'TKClass#1#全部题库@-1;医学基础@1'
    assert callback(s, url, page, 'TK#2#1') == 'TK#2#医学基础题库@1'
    assert callback(s, url, page, 'Subject#1#1') == 'Subject#1#全部科目@-1;默认科目@1'
    assert callback(s, url, page, 'Chapter#1#1#1') == 'Chapter#1#全部章节@-1;第一章@1000'
    assert callback(s, url, page, 'Style#1#1#1#1000') == 'Style#1#A1/A2型题@1;X型题@4;判断题@7'
    assert callback(s, url, page, 'TestNum#1#1#1#1000#1') == 'TestNum#1#7'
    # 试用版：要 7 道只抽 5 道；关键字只取题干含它的题
    r = draw(site, s, examlogid, [(ATEST, 7)])
    assert exam_row(site, examlogid, 'TestNum')[0] == 5
    assert callback(s, url, s.get(url), 'TestNum#1#1#1#1000#1') == 'TestNum#1#2'  # 已在试卷中的不再计入
    page = s.get(url)
    callback(s, url, page, 'button#1@1@1000@%d@5@题3' % PDTEST)
    shown = post_form(s, url, {}, 'btnCreatTest', page=page)
    assert '从题库中抽取了1道试题' in shown.text and '判断题3' in shown.text


def test_modify_changes_the_name_and_keeps_the_paper(site):
    s, _ = site.login()
    examlogid = make_exam(site, s, '待修改试卷')
    url = site.url('Admin_ExamLog.aspx?Action=modi&ExamLogID=%d' % examlogid)
    page = s.get(url)
    assert 'value="待修改试卷"' in page.text and '2099-12-31 18:00:00' in page.text
    r = post_form(s, url, {'txbExamName': '已修改试卷', 'txbExamMinutes': '45'}, 'btnOK', page=page)
    assert '已修改试卷' in r.text and '待修改试卷' not in r.text
    assert exam_row(site, examlogid, 'ExamName,ExamMinutes,TestNum,Score,ExamEndTime') == ('已修改试卷', 45, 10, 10, '2099-12-31 18:00:00')


def test_copy_exam_copies_the_paper(site):
    s, _ = site.login()
    examlogid = make_exam(site, s, '原试卷')
    r = s.get(site.url('Admin_ExamLog_Manage.aspx?Action=copy&ExamLogID=%d' % examlogid))
    assert '原试卷拷贝1' in r.text and not alert(r)
    newid = exam_id(site, '原试卷拷贝1')
    assert newid > examlogid and exam_row(site, newid, 'TestNum,Score,TKFileName') == (10, 10, 'ExamLogTest_%d.db' % newid)
    con = paper(site, newid)
    assert con.execute("SELECT COUNT(*) FROM AllTest").fetchone()[0] == 10
    con.close()
    r = s.get(site.url('Admin_ExamLog_Test.aspx?ExamLogID=%d' % newid))
    assert len(re.findall(r'name="cbbAllTestid_\d+"', r.text)) == 10


def test_delete_exam_removes_row_and_paper(site):
    s, _ = site.login()
    examlogid = make_exam(site, s, '将删除试卷', start='2098-01-01 08:00:00')
    f = os.path.join(site.path, 'ExamMaindb', 'ExamLogTest_%d.db' % examlogid)
    assert os.path.exists(f)
    r = s.get(site.url('Admin_ExamLog_Manage.aspx?Action=del&ExamLogID=%d' % examlogid))
    assert '将删除试卷' not in r.text and exam_row(site, examlogid) is None
    assert not os.path.exists(f)
    backups = [n for _, _, names in os.walk(os.path.join(site.path, 'BackupExam')) for n in names]
    assert any('ExamLogTest_%d_' % examlogid in n for n in backups)


def test_delete_refused_while_exam_is_running_and_open_end(site):
    s, _ = site.login()
    examlogid = make_exam(site, s, '进行中试卷')
    manage = site.url('Admin_ExamLog_Manage.aspx?Action=%s&ExamLogID=' + str(examlogid))
    r = s.get(manage % 'del')
    assert '试卷进行中试卷正在考试中,无法删除！' in alert(r)
    assert exam_row(site, examlogid) is not None
    # 结束考试后可删除；结束/开放只改 IsExamEnd
    r = s.get(manage % 'endtest')
    assert exam_row(site, examlogid)[3] == 'TRUE' and 'Action=opentest&ExamLogID=%d' % examlogid in r.text
    r = s.get(manage % 'opentest')
    assert exam_row(site, examlogid)[3] == 'FALSE' and 'Action=endtest&ExamLogID=%d' % examlogid in r.text
    s.get(manage % 'endtest')
    s.get(manage % 'del')
    assert exam_row(site, examlogid) is None


def test_paper_delete_replace_and_clear(site):
    s, _ = site.login()
    examlogid = make_exam(site, s, '试题维护试卷')
    test_url = site.url('Admin_ExamLog_Test.aspx?ExamLogID=%d' % examlogid)
    con = paper(site, examlogid)
    ids = [r[0] for r in con.execute("SELECT AllTestid FROM AllTest WHERE TableName='ATEST' ORDER BY AllTestid")]
    con.close()
    r = s.get(test_url + '&Action=del&AllTestid=%d' % ids[0])
    assert len(re.findall(r'name="cbbAllTestid_\d+"', r.text)) == 9
    assert exam_row(site, examlogid, 'TestNum,Score') == (9, 9)
    # 替换：抽一道同题型的新题换下原题
    con = paper(site, examlogid)
    old = con.execute("SELECT OldAllTestid FROM AllTest WHERE AllTestid=?", (ids[1],)).fetchone()[0]
    before = {r[0] for r in con.execute("SELECT OldAllTestid FROM AllTest WHERE TableName='ATEST'")}
    con.close()
    url = site.url('Admin_ExamLog_TestAdd.aspx?ExamLogID=%d&TKID=1&StyleID=%d&AllTestid=%d' % (examlogid, ATEST, ids[1]))
    page = s.get(url)
    assert 'value="替换选定试题"' in page.text
    assert callback(s, url, page, 'button#1@1@1000@%d@1@' % ATEST) == 'button_OK'
    shown = post_form(s, url, {}, 'btnCreatTest', page=page)
    box = re.search(r'name="(gvTest\$\w+\$cbbAllTestid_\d+)"[^>]*value="(\d+)"', shown.text)
    r = post_form(s, url, {box.group(1): box.group(2)}, 'btnAddSelect', page=shown)
    assert r.url.startswith(test_url)
    con = paper(site, examlogid)
    after = {r[0] for r in con.execute("SELECT OldAllTestid FROM AllTest WHERE TableName='ATEST'")}
    assert con.execute("SELECT COUNT(*) FROM AllTest WHERE AllTestid=?", (ids[1],)).fetchone()[0] == 0
    con.close()
    assert len(after) == 4 and old not in after and len(after - before) == 1
    assert exam_row(site, examlogid, 'TestNum,Score') == (9, 9)
    r = post_form(s, test_url, {}, 'btnDelAllTest')
    assert 'name="cbbAllTestid_' not in r.text and exam_row(site, examlogid, 'TestNum,Score') == (0, 0)


def test_type_score_change_updates_the_exam_total(site):
    s, _ = site.login()
    examlogid = make_exam(site, s, '分值试卷')
    url = site.url('Admin_ExamStyle.aspx?ExamLogID=%d' % examlogid)

    def update(score):
        edit = post_form(s, url, {}, page=s.get(url), event_target='grvStyle', event_argument='Edit$0')
        boxes = re.findall(r'<input type="text" value="([^"]*)" name="([^"]+)"', edit.text)
        assert [v for v, _ in boxes][:2] == ['A1/A2型题', '1' if score == '3' else '3']
        return post_form(s, url, {boxes[1][1]: score}, page=edit, event_target='grvStyle', event_argument='Update$0')

    r = update('3')
    assert re.search(r'<td>A1/A2型题</td><td>3</td>', r.text)
    assert exam_row(site, examlogid, 'TestNum,Score') == (10, 20)
    r = s.get(site.url('Admin_ExamLog_Test.aspx?ExamLogID=%d' % examlogid))
    assert r.text.count('align="center">1</td><td class="forumrow" align="center">3</td>') == 5  # 小题数、分数
    assert '请输入大于0的值！' in alert(update('0'))
    assert exam_row(site, examlogid, 'Score')[0] == 20


def test_print_and_word_export(site):
    s, _ = site.login()
    examlogid = make_exam(site, s, '打印试卷', styles=(ATEST, XTEST))
    url = site.url('Admin_ExamLog_ShowAllTest.aspx?ExamLogID=%d' % examlogid)
    r = s.get(url)
    assert r.status_code == 200 and '打印试卷' in r.text
    assert r.text.count('单选题') == 5 and r.text.count('多选题') == 5 and '<b>10.</b>' in r.text
    w = post_form(s, url, {}, 'btnExport2Word', page=r)
    assert 'ms-word' in w.headers['Content-Type']
    assert '多选题' in w.content.decode('gb2312')


def test_add_rules_and_search(site):
    s, _ = site.login()
    assert '请输入试卷名称！' in alert(add_exam(site, s, ''))
    assert '考试结束时间必须晚于开始时间！' in alert(add_exam(site, s, '时间颠倒', start='2099-01-02 08:00:00', end='2099-01-01 08:00:00'))
    assert '请正确填写考试时长（分钟）！' in alert(add_exam(site, s, '时长为零', minutes='0'))
    add_exam(site, s, '重名试卷')
    assert '试卷名称已存在，请换一个名称！' in alert(add_exam(site, s, '重名试卷'))
    con = site.db()
    assert con.execute("SELECT COUNT(*) FROM ExamLog WHERE ExamName IN ('时间颠倒','时长为零','重名试卷','')").fetchone()[0] == 1
    con.close()
    add_exam(site, s, '外科试卷', start='2031-05-06 08:00:00')
    url = site.url('Admin_ExamLog_Manage.aspx')
    assert '请填写查询条件' in alert(post_form(s, url, {}, 'btnFind'))
    r = post_form(s, url, {'txbExamName': '外科'}, 'btnFind')
    assert '外科试卷' in r.text and '重名试卷' not in r.text and '查询到1条符合条件的数据' in r.text
    # 查询结果中的操作链接带着查询条件回到本页
    link = html.unescape(re.search(r"href='(Admin_ExamLog_Manage.aspx\?Action=endtest[^']*)'", r.text).group(1))
    r = s.get(site.url(link))
    assert r.status_code == 200 and '查询到1条符合条件的数据' in r.text and 'value="外科"' in r.text
    assert exam_row(site, exam_id(site, '外科试卷'))[3] == 'TRUE'
    r = post_form(s, url, {'ddlYear': '2031', 'ddlMonth': '05'}, 'btnFind')
    assert '外科试卷' in r.text and '重名试卷' not in r.text
    # 未登录不能进入
    r = site.session().get(site.url('Admin_ExamLog.aspx?Action=add'))
    assert "window.top.location='Admin_Login.aspx'" in r.text and 'txbExamName' not in r.text


def test_drawn_list_belongs_to_its_own_page(site):
    s, _ = site.login()
    seed_bank(site)
    add_exam(site, s, '各自抽题试卷')
    examlogid = exam_id(site, '各自抽题试卷')
    url = site.url('Admin_ExamLog_TestAdd.aspx?ExamLogID=%d' % examlogid)
    page = s.get(url)
    assert callback(s, url, page, 'button#1@1@1000@%d@5@' % ATEST) == 'button_OK'
    # 另一位管理员此时打开抽题页，不影响这一页抽出的试题
    other, _ = site.login()
    assert other.get(url).status_code == 200
    shown = post_form(s, url, {}, 'btnCreatTest', page=page)
    assert '从题库中抽取了5道试题' in shown.text
    post_form(s, url, {}, 'btnAddAll', page=shown)
    assert exam_row(site, examlogid, 'TestNum')[0] == 5


def test_replace_without_a_selected_question_keeps_the_original(site):
    s, _ = site.login()
    examlogid = make_exam(site, s, '替换未选试卷')
    con = paper(site, examlogid)
    aid = con.execute("SELECT AllTestid FROM AllTest WHERE TableName='ATEST' ORDER BY AllTestid").fetchone()[0]
    con.close()
    url = site.url('Admin_ExamLog_TestAdd.aspx?ExamLogID=%d&TKID=1&StyleID=%d&AllTestid=%d' % (examlogid, ATEST, aid))
    page = s.get(url)
    assert callback(s, url, page, 'button#1@1@1000@%d@1@' % ATEST) == 'button_OK'
    shown = post_form(s, url, {}, 'btnCreatTest', page=page)
    assert 'cbbAllTestid_' in shown.text
    post_form(s, url, {}, 'btnAddSelect', page=shown)  # 没有勾选任何试题
    con = paper(site, examlogid)
    assert con.execute("SELECT COUNT(*) FROM AllTest WHERE AllTestid=?", (aid,)).fetchone()[0] == 1
    con.close()
    assert exam_row(site, examlogid, 'TestNum,Score') == (10, 10)


def seed_a3(site):
    """在题库文件中放入两道含“甲亢”的病例组型题：A3/A4型题（StyleID 3）与另设的同类型题型“A4型题”（StyleID 8）各一道；
    第一小题 7 个选项，第二小题 5 个。只放一次，返回 {StyleID: 题库中的 AllTestid}。"""
    con = site.db('TKdb/YXJC.dll')
    if con.execute("SELECT COUNT(*) FROM Style WHERE StyleID=8").fetchone()[0] == 0:
        con.execute("INSERT INTO Style (StyleID, Style, Explain, Score, Type, Sortid, Enabled) VALUES (8, 'A4型题', '', 1, 'A3TEST', 8, 'TRUE')")
        for style in (3, 8):
            tid = con.execute("SELECT IFNULL(MAX(A3Testid),0)+1 FROM A3Test").fetchone()[0]
            con.execute("INSERT INTO A3Test (A3Testid, FrontTitle) VALUES (?,?)", (tid, '甲亢病例%d' % style))
            con.execute("INSERT INTO A3TestItem (A3TestID, MainTitle, ItemOrder, A, B, C, D, E, F, G, Answer, ItemNum) "
                        "VALUES (?,'第一问',1,'甲','乙','丙','丁','戊','己','庚','G',7)", (tid,))
            con.execute("INSERT INTO A3TestItem (A3TestID, MainTitle, ItemOrder, A, B, C, D, E, F, G, Answer, ItemNum) "
                        "VALUES (?,'第二问',2,'甲','乙','丙','丁','戊','','','A',5)", (tid,))
            con.execute("INSERT INTO AllTest (TableName, TableID, StyleID, Cptid, Sbjid, SrcID) VALUES ('A3TEST',?,?,1000,1,1)", (tid, style))
        con.commit()
    ids = dict(con.execute("SELECT StyleID, AllTestid FROM AllTest WHERE TableName='A3TEST'").fetchall())
    con.close()
    return ids


def test_keyword_draw_of_case_groups_keeps_to_the_chosen_style(site):
    s, _ = site.login()
    ids = seed_a3(site)
    add_exam(site, s, '病例组关键字试卷')
    examlogid = exam_id(site, '病例组关键字试卷')
    url = site.url('Admin_ExamLog_TestAdd.aspx?ExamLogID=%d' % examlogid)
    page = s.get(url)
    assert callback(s, url, page, 'button#1@1@1000@3@5@甲亢') == 'button_OK'
    shown = post_form(s, url, {}, 'btnCreatTest', page=page)
    assert sorted(int(i) for i in re.findall(r'name="gvTest\$\w+\$cbbAllTestid_(\d+)"', shown.text)) == [ids[3]]


def test_case_group_items_keep_their_own_options_in_the_paper(site):
    s, _ = site.login()
    ids = seed_a3(site)
    add_exam(site, s, '病例组选项试卷')
    examlogid = exam_id(site, '病例组选项试卷')
    url = site.url('Admin_ExamLog_TestAdd.aspx?ExamLogID=%d' % examlogid)
    page = s.get(url)
    assert callback(s, url, page, 'button#1@1@1000@3@1@') == 'button_OK'
    shown = post_form(s, url, {}, 'btnCreatTest', page=page)
    assert 'cbbAllTestid_%d' % ids[3] in shown.text
    post_form(s, url, {}, 'btnAddAll', page=shown)
    con = paper(site, examlogid)
    rows = con.execute("SELECT MainTitle, G, ItemNum FROM A3TestItem ORDER BY ItemOrder").fetchall()
    con.close()
    assert rows == [('第一问', '庚', 7), ('第二问', '', 5)]


def test_print_question_with_upper_case_image_name(site):
    s, _ = site.login()
    examlogid = make_exam(site, s, '大写图名试卷', styles=(ATEST,))
    con = paper(site, examlogid)
    aid, tid = con.execute("SELECT AllTestid, TableID FROM AllTest WHERE TableName='ATEST' ORDER BY AllTestid").fetchone()
    con.execute("UPDATE ATest SET MainTitle='看图作答[P1.GIF]' WHERE ATestid=?", (tid,))
    con.execute("UPDATE AllTest SET Imgid=1 WHERE AllTestid=?", (aid,))
    con.commit()
    con.close()
    r = s.get(site.url('Admin_ExamLog_ShowAllTest.aspx?ExamLogID=%d' % examlogid), timeout=30)
    assert r.status_code == 200 and "ImgDir_YXJC/P1.GIF'" in r.text and '[P1.GIF]' not in r.text
