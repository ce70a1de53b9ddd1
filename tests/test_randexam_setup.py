"""随机命题（RandExamLog）的设置：建卷、抽题规则、题型分值、必选题，以及列表中的修改、复制、删除、开放与结束。

create_rand_exam(site, s) 经这些页面建立一份带两条抽题规则与一道必选题的随机试卷，供考试流程的测试导入使用。"""
import os
import re
import shutil

from conftest import hidden_fields, post_form

ATEST_STYLE, PDTEST_STYLE = 1, 7


def add_bank_questions(site, n=4):
    """在测试副本的题库文件 TKdb/YXJC.dll 中放入 A1/A2 型题与判断题各 n 道（第一章，科目 1，来源 1）；已有则不再放。"""
    con = site.db('TKdb/YXJC.dll')
    have = con.execute("SELECT COUNT(*) FROM AllTest WHERE TableName IN ('ATEST','PDTEST')").fetchone()[0]
    if have < 2 * n:
        for k in range(1, n + 1):
            aid = con.execute("SELECT IFNULL(MAX(ATestid),0)+1 FROM ATest").fetchone()[0]
            con.execute("INSERT INTO ATest (ATestid, Maintitle, A, B, C, D, E, Answer, ItemNum) VALUES (?,?,?,?,?,?,?,?,5)",
                        (aid, '单选题干%d' % k, '甲', '乙', '丙', '丁', '戊', 'ABCDE'[k % 5]))
            con.execute("INSERT INTO AllTest (TableName, TableID, StyleID, Cptid, Sbjid, SrcID) VALUES ('ATEST',?,?,1000,1,1)",
                        (aid, ATEST_STYLE))
            pid = con.execute("SELECT IFNULL(MAX(PDTestid),0)+1 FROM PDTest").fetchone()[0]
            con.execute("INSERT INTO PDTest (PDTestid, MainTitle, A, B, Answer) VALUES (?,?,'对','错',?)",
                        (pid, '判断题干%d' % k, 'AB'[k % 2]))
            con.execute("INSERT INTO AllTest (TableName, TableID, StyleID, Cptid, Sbjid, SrcID) VALUES ('PDTEST',?,?,1000,1,1)",
                        (pid, PDTEST_STYLE))
        con.commit()
    con.close()


def callback(s, url, page, arg):
    """以 ASP.NET 客户端回调的方式（__CALLBACKID/__CALLBACKPARAM）向页面发出 arg，返回应答正文。"""
    fields = hidden_fields(page.text)
    fields.update({'__CALLBACKID': '__Page', '__CALLBACKPARAM': arg})
    r = s.post(url, data=fields, headers={'Referer': url})
    assert r.status_code == 200, r.text[:2000]
    return r.text


def rand_exam_id(site, name):
    con = site.db()
    row = con.execute("SELECT RandExamLogID FROM RandExamLog WHERE ExamName=?", (name,)).fetchone()
    con.close()
    return row and row[0]


def add_rand_exam(site, s, name, start='2020-01-01 08:00:00', end='2099-12-31 18:00:00', minutes='90', **extra):
    """经 Admin_RandExamLog.aspx（添加，与列表页的“添加试卷”同一链接）建卷，返回应答与新卷编号。"""
    url = site.url('Admin_RandExamLog.aspx?GoUrl=Admin_RandExamLog.aspx')
    values = {'txbExamName': name, 'txbExamStartTime': start, 'txbExamEndTime': end, 'txbExamMinutes': minutes,
              'txbReadMe': '考试说明', 'cbIsOpenScore': 'on'}
    values.update(extra)
    r = post_form(s, url, values, 'btnOK')
    return r, rand_exam_id(site, name)


def add_rules(site, s, exam_id, rules):
    """经 Admin_RandExamLog_TestAdd.aspx 的“添加”回调一次加入多组抽题规则：rules 为 (TKID, Sbjid, Cptid, Styleid, 题量)。"""
    url = site.url('Admin_RandExamLog_TestAdd.aspx?ExamLogID=%d' % exam_id)
    page = s.get(url)
    arg = 'button' + ''.join('#%d@%d@%d@%d@%d@%d' % (r + (i + 1,)) for i, r in enumerate(rules))
    return callback(s, url, page, arg)


def add_mandatory(site, s, exam_id, styleid=ATEST_STYLE, num=1, query=''):
    """经 Admin_RandExamLog_Test1 → Admin_RandExamLog_TestAdd1 抽取 num 道题并全部加为必选题。"""
    test1 = site.url('Admin_RandExamLog_Test1.aspx?RandExamLogID=%d' % exam_id)
    r = post_form(s, test1, {}, 'btnAdd')
    assert 'Admin_RandExamLog_TestAdd1.aspx' in r.url
    url = site.url('Admin_RandExamLog_TestAdd1.aspx?RandExamLogID=%d' % exam_id + query)
    choice = {'ddlTKClass1': '-1', 'ddlTK1': '1', 'ddlSubject1': '1', 'ddlChapter1': '1000',
              'ddlStyle1': str(styleid), 'tbxTestNum1': str(num)}
    r = post_form(s, url, choice, 'btnCreatTest', page=s.get(url))
    drawn = re.findall(r'name="cbbAllTestid" value=\'?"?(\d+)', r.text)
    r = post_form(s, url, {}, 'btnAddAll', page=r)
    return r, drawn


def set_type_score(site, s, exam_id, score):
    """经 Admin_RandExamStyle 的表格把第一种题型（A1/A2 型题）的每题分值改为 score，返回应答。"""
    url = site.url('Admin_RandExamStyle.aspx?RandExamLogID=%d' % exam_id)
    r = post_form(s, url, {}, event_target='grvStyle', event_argument='Edit$0')
    field = re.search(r'value="1" name="(grvStyle\$ctl02\$ctl\d+)" title="每题分值"', r.text).group(1)
    return post_form(s, url, {field: score}, page=r, event_target='grvStyle$ctl02$ctl00')


def create_rand_exam(site, s, name='随机测验', score=None):
    """建立一份随机试卷：A1/A2 型题 2 道与判断题 3 道两条规则（给出 score 时 A1/A2 型题每题改为该分值），
    另加 1 道 A1/A2 型必选题。返回试卷编号。"""
    add_bank_questions(site)
    r, exam_id = add_rand_exam(site, s, name)
    assert exam_id, r.text[:2000]
    add_rules(site, s, exam_id, [(1, 1, 1000, ATEST_STYLE, 2), (1, 1, 1000, PDTEST_STYLE, 3)])
    if score:
        set_type_score(site, s, exam_id, score)
    add_mandatory(site, s, exam_id)
    return exam_id


def exam_row(site, exam_id, cols='*'):
    con = site.db()
    con.row_factory = __import__('sqlite3').Row
    row = con.execute('SELECT %s FROM RandExamLog WHERE RandExamLogID=?' % cols, (exam_id,)).fetchone()
    con.close()
    return row


def ranges(site, exam_id):
    con = site.db()
    rows = con.execute('SELECT Sbjid, Cptid, Styleid, TestNum, Score FROM RandExamRange WHERE RandExamLogID=? ORDER BY Styleid',
                       (exam_id,)).fetchall()
    con.close()
    return rows


def paper_file(site, exam_id):
    return os.path.join(site.path, 'ExamMaindb', 'RandExamLogTest_%d.db' % exam_id)


def mandatory(site, exam_id):
    con = site.db(paper_file(site, exam_id))
    rows = con.execute('SELECT A.OldAllTestid, A.TableName, B.Style, B.Score FROM AllTest A JOIN Style B ON A.StyleID=B.StyleID').fetchall()
    con.close()
    return rows


def manage_row(text, exam_id):
    """列表页中某试卷一行的各格文字：编号、名称、题量、总分、开始、结束、时长、已结束、操作…"""
    for row in re.findall(r'<tr>(.*?)</tr>', text, re.S):
        cells = [re.sub(r'<[^>]+>', '', c).strip() for c in re.findall(r'<td class="forumrow"[^>]*>(.*?)</td>', row, re.S)]
        if len(cells) > 2 and cells[1] == str(exam_id):
            return cells[1:]
    return []


# ---- 各项工作 ----

def test_admin_creates_rand_exam_and_it_is_listed(site):
    s, _ = site.login()
    add_bank_questions(site)
    r, exam_id = add_rand_exam(site, s, '内科随机考试', minutes='45')
    assert '试卷添加成功' in r.text
    row = exam_row(site, exam_id)
    assert (row['ExamStartTime'], row['ExamEndTime'], row['ExamMinutes']) == ('2020-01-01 08:00:00', '2099-12-31 18:00:00', 45)
    assert (row['IsExamEnd'], row['IsOpenScore'], row['IsViewDetailTest'], row['AddUserID'], row['ReadMe']) == \
        ('FALSE', 'TRUE', 'FALSE', 1, '考试说明')
    assert os.path.getsize(paper_file(site, exam_id)) > 0  # 必选题数据库随卷建立
    text = s.get(site.url('Admin_RandExamLog_Manage.aspx')).text
    line = manage_row(text, exam_id)
    assert line[1].startswith('内科随机考试') and line[4:8] == ['2020-01-01 08:00:00', '2099-12-31 18:00:00', '45分钟', '否']
    assert '数据文件已损坏' not in line[-1] and 'Admin_RandExamLog.aspx?Action=modi&RandExamLogID=%d' % exam_id in text


def test_two_draw_rules_are_listed_with_counts_and_scores(site):
    s, _ = site.login()
    add_bank_questions(site)
    _, exam_id = add_rand_exam(site, s, '抽题规则试卷')
    result = add_rules(site, s, exam_id, [(1, 1, 1000, ATEST_STYLE, 2), (1, 1, 1000, PDTEST_STYLE, 3)])
    assert '第 1 组，第 2 组，添加成功' in result
    assert ranges(site, exam_id) == [(1, 1000, ATEST_STYLE, 2, 1.0), (1, 1000, PDTEST_STYLE, 3, 1.0)]
    text = s.get(site.url('Admin_RandExamLog_Test.aspx?RandExamLogID=%d' % exam_id)).text
    cells = [re.sub(r'<[^>]+>', '', c) for c in re.findall(r'<td class="forumrow"[^>]*>(.*?)</td>', text)]
    assert cells[2:7] == ['医学基础题库_默认科目_第一章', 'A1/A2型题', 'A1/A2型题', '2', '2']
    assert cells[10:15] == ['医学基础题库_默认科目_第一章', '判断题', '判断题', '3', '3']
    # 列表页的题量与总分来自规则（加上必选题）
    line = manage_row(s.get(site.url('Admin_RandExamLog_Manage.aspx')).text, exam_id)
    assert line[2:4] == ['5', '5']


def test_mandatory_question_is_kept_in_the_exam_file(site):
    s, _ = site.login()
    add_bank_questions(site)
    _, exam_id = add_rand_exam(site, s, '必选题试卷')
    r, drawn = add_mandatory(site, s, exam_id)
    assert len(drawn) == 1 and 'Admin_RandExamLog_Test1.aspx' in r.url
    assert mandatory(site, exam_id) == [(int(drawn[0]), 'ATEST', 'A1/A2型题', 1.0)]
    assert 'A1/A2型题' in r.text and '单选题干' in r.text  # Test1 列出它
    assert tuple(exam_row(site, exam_id, 'TestNum, Score')) == (1, 1.0)
    info = s.get(site.url('Admin_RandExamLog_TestInfo.aspx?RandExamLogID=%d' % exam_id)).text
    assert re.search(r'A1/A2型题</td>\s*<td[^>]*>1</td>\s*<td[^>]*>1</td>', info)


def test_type_score_set_in_rand_exam_style(site):
    s, _ = site.login()
    exam_id = create_rand_exam(site, s, '题型分值试卷')
    r = set_type_score(site, s, exam_id, '2.5')
    assert r.status_code == 200 and '2.5' in r.text
    assert ranges(site, exam_id)[0][4] == 2.5
    text = s.get(site.url('Admin_RandExamLog_Test.aspx?RandExamLogID=%d' % exam_id)).text
    assert re.search(r'A1/A2型题</td><td class="forumrow" align="center">2</td><td class="forumrow" align="center">5</td>', text)


def test_edit_copy_and_delete_a_rand_exam(site):
    s, _ = site.login()
    exam_id = create_rand_exam(site, s, '待编辑试卷')
    # 修改
    url = site.url('Admin_RandExamLog.aspx?Action=modi&RandExamLogID=%d' % exam_id)
    page = s.get(url)
    assert 'value="待编辑试卷"' in page.text
    r = post_form(s, url, {'txbExamName': '已编辑试卷', 'txbExamMinutes': '30', 'cbIsViewDetailTest': 'on'}, 'btnOK', page=page)
    assert '试卷修改成功' in r.text
    row = exam_row(site, exam_id)
    assert (row['ExamName'], row['ExamMinutes'], row['IsViewDetailTest'], row['TestNum']) == ('已编辑试卷', 30, 'TRUE', 1)
    # 复制：新卷带着规则与必选题库
    manage = site.url('Admin_RandExamLog_Manage.aspx')
    r = s.get(manage + '?Action=copy&RandExamLogID=%d' % exam_id)
    copy_id = rand_exam_id(site, '已编辑试卷拷贝1')
    assert copy_id and '已编辑试卷拷贝1' in r.text
    assert ranges(site, copy_id) == ranges(site, exam_id)
    assert mandatory(site, copy_id) == mandatory(site, exam_id)
    assert manage_row(r.text, copy_id)[2:4] == ['6', '6'] and '数据文件已损坏' not in manage_row(r.text, copy_id)[-1]
    # 删除：考试进行中不能删；结束后删除试卷、规则与必选题库
    r = s.get(manage + '?Action=del&RandExamLogID=%d' % copy_id)
    assert '正在考试中,无法删除' in r.text and exam_row(site, copy_id)
    s.get(manage + '?Action=endtest&RandExamLogID=%d' % copy_id)
    assert exam_row(site, copy_id, 'IsExamEnd')[0] == 'TRUE'
    r = s.get(manage + '?Action=del&RandExamLogID=%d' % copy_id)
    assert exam_row(site, copy_id) is None and ranges(site, copy_id) == []
    assert not os.path.exists(paper_file(site, copy_id)) and '必选题数据库不存在' not in r.text
    assert os.path.exists(paper_file(site, exam_id))
    s.get(manage + '?Action=opentest&RandExamLogID=%d' % copy_id)


# ---- 这些工作所依赖的规则与出错路径 ----

def test_exam_form_refuses_bad_input(site):
    s, _ = site.login()
    r, exam_id = add_rand_exam(site, s, '')
    assert '请输入试卷名称' in r.text and exam_id is None
    r, exam_id = add_rand_exam(site, s, '时间颠倒', start='2030-01-02 08:00:00', end='2030-01-01 08:00:00')
    assert '结束时间必须晚于开始时间' in r.text and exam_id is None
    r, exam_id = add_rand_exam(site, s, '时长不对', minutes='半小时')
    assert '考试时长' in r.text and exam_id is None


def test_draw_rules_merge_conflict_cap_modify_and_delete(site):
    s, _ = site.login()
    add_bank_questions(site)
    _, exam_id = add_rand_exam(site, s, '规则校验试卷')
    add_rules(site, s, exam_id, [(1, 1, 1000, ATEST_STYLE, 2)])
    # 同一范围再加：题量累加，不另起一行
    add_rules(site, s, exam_id, [(1, 1, 1000, ATEST_STYLE, 1)])
    assert ranges(site, exam_id) == [(1, 1000, ATEST_STYLE, 3, 1.0)]
    # 已有某科目的规则，不能再加同题型的“全部科目”
    result = add_rules(site, s, exam_id, [(1, -1, -1, ATEST_STYLE, 1)])
    assert '已经添加了科目“默认科目”的试题，不能再添加此科目的全部科目的试题' in result
    # 全卷不超过 500 题；没有题量时提示
    assert '不能超过500题' in add_rules(site, s, exam_id, [(1, 1, 1000, PDTEST_STYLE, 498)])
    assert '请输入题量' in add_rules(site, s, exam_id, [])
    add_rules(site, s, exam_id, [(1, 1, 1000, PDTEST_STYLE, 0)])
    assert ranges(site, exam_id) == [(1, 1000, ATEST_STYLE, 3, 1.0)]
    # 修改一条规则的题量
    con = site.db()
    range_id = con.execute('SELECT RandExamRangeID FROM RandExamRange WHERE RandExamLogID=?', (exam_id,)).fetchone()[0]
    con.close()
    url = site.url('Admin_RandExamLog_TestAdd.aspx?Action=modi&RandExamRangeID=%d&TKID=1&ExamLogID=%d' % (range_id, exam_id))
    page = s.get(url)
    assert 'value="3"' in page.text and '(4)' in page.text  # 现有题量与题库中的可抽数
    r = post_form(s, url, {'tbxTestNum1': '1'}, 'btnOK', page=page)
    assert 'Admin_RandExamLog_Test.aspx' in r.url
    assert ranges(site, exam_id) == [(1, 1000, ATEST_STYLE, 1, 1.0)]
    # 删除规则
    con = site.db()
    range_id = con.execute('SELECT RandExamRangeID FROM RandExamRange WHERE RandExamLogID=?', (exam_id,)).fetchone()[0]
    con.close()
    s.get(site.url('Admin_RandExamLog_Test.aspx?Action=del&RandExamLogID=%d&RandExamRangeID=%d' % (exam_id, range_id)))
    assert ranges(site, exam_id) == []


def test_mandatory_question_excluded_from_draw_replaced_and_deleted(site):
    s, _ = site.login()
    add_bank_questions(site)
    _, exam_id = add_rand_exam(site, s, '必选题替换试卷')
    url = site.url('Admin_RandExamLog_TestAdd1.aspx?RandExamLogID=%d' % exam_id)
    # 只列出试卷抽题规则中有的题型：没有规则时无可选题型，有 A1/A2 型题规则时只列它（不列判断题）
    assert callback(s, url, s.get(url), 'Style#1#1#1#1000').endswith('|Style#1#无@-2')
    add_rules(site, s, exam_id, [(1, 1, 1000, ATEST_STYLE, 1)])
    assert callback(s, url, s.get(url), 'Style#1#1#1#-1').endswith('|Style#1#A1/A2型题@%d' % ATEST_STYLE)
    _, drawn = add_mandatory(site, s, exam_id)
    # 已选为必选题的试题不再计入可抽数
    assert callback(s, url, s.get(url), 'TestNum#1#1#1#1000#%d' % ATEST_STYLE).endswith('TestNum#1#3')
    # 替换：换上另一道同题型的题
    con = site.db(paper_file(site, exam_id))
    new_id = con.execute('SELECT AllTestid FROM AllTest').fetchone()[0]
    con.close()
    r, drawn2 = add_mandatory(site, s, exam_id, query='&TKID=1&StyleID=%d&AllTestid=%d' % (ATEST_STYLE, new_id))
    assert drawn2 and drawn2 != drawn
    assert mandatory(site, exam_id) == [(int(drawn2[0]), 'ATEST', 'A1/A2型题', 1.0)]
    # 删除
    con = site.db(paper_file(site, exam_id))
    new_id = con.execute('SELECT AllTestid FROM AllTest').fetchone()[0]
    con.close()
    s.get(site.url('Admin_RandExamLog_Test1.aspx?Action=del&AllTestid=%d&RandExamLogID=%d' % (new_id, exam_id)))
    assert mandatory(site, exam_id) == []


def test_search_lists_matches_and_their_links_work(site):
    s, _ = site.login()
    _, exam_id = add_rand_exam(site, s, '查找用试卷', start='2021-03-04 08:00:00')
    add_rand_exam(site, s, '别的试卷', start='2022-05-06 08:00:00')
    manage = site.url('Admin_RandExamLog_Manage.aspx')
    r = post_form(s, manage, {}, 'btnFind')
    assert '请填写查询条件' in r.text
    r = post_form(s, manage, {'txbExamName': '查找用'}, 'btnFind')
    assert '查询到1条符合条件的数据' in r.text and manage_row(r.text, exam_id) and '别的试卷' not in r.text
    r = post_form(s, manage, {'ddlYear': '2021'}, 'btnFind')
    assert '查询到1条符合条件的数据' in r.text and manage_row(r.text, exam_id)
    # 结果中的操作链接带着查询条件（月、日为“全部”），打开后仍是这次查询
    link = html_unescape(re.search(r"href='(Admin_RandExamLog_Manage\.aspx\?Action=endtest[^']*)'", r.text).group(1))
    r = s.get(site.url(link))
    assert r.status_code == 200 and exam_row(site, exam_id, 'IsExamEnd')[0] == 'TRUE'
    assert '查询到1条符合条件的数据' in r.text and manage_row(r.text, exam_id)[7] == '是'


def html_unescape(text):
    import html
    return html.unescape(text)


def test_exam_set_up_here_is_drawn_for_an_enrolled_examinee(site):
    # 设置页面建的卷与考试流程相接：添加考生后，考生抽到的卷含必选题与每条规则的题量
    import hashlib
    s, _ = site.login()
    exam_id = create_rand_exam(site, s, '随机联考', score='2')
    # 必选题带着试卷设的题型分值，试卷总分随之
    assert mandatory(site, exam_id)[0][3] == 2.0 and exam_row(site, exam_id, 'Score')[0] == 2.0
    con = site.db()
    uid = con.execute("INSERT INTO TestUser (UserNO,UserName,UserPSW,UserPower) VALUES ('rk01','考生甲',?,2)",
                      (hashlib.md5(b'123').hexdigest(),)).lastrowid
    con.commit()
    con.close()
    url = site.url('Admin_RandExamLog_UserAdd.aspx?RandExamLogID=%d' % exam_id)
    r = post_form(s, url, {'cbbUserID_%d' % uid: str(uid)}, 'btnAddSelectUser')
    assert '成功添加指定的考生' in r.text
    e = site.session()
    post_form(e, site.url('Login.aspx'), {'tbxUserNo': 'rk01', 'txbUserPSW': '123'}, 'btnLogin')
    paper = e.get(site.url('RandExam_Test.aspx?RandExamLogID=%d' % exam_id)).text
    titles = re.findall(r"<span id=color_\S+ name=color_\S+ style='color: #000000'>(.*?)</span>", paper)
    con = site.db('TKdb/YXJC.dll')
    must = con.execute("SELECT B.Maintitle FROM AllTest A JOIN ATest B ON A.TableID=B.ATestid WHERE A.AllTestid=?",
                       (mandatory(site, exam_id)[0][0],)).fetchone()[0]
    con.close()
    assert must in titles
    assert len([t for t in titles if t.startswith('单选题干')]) == 2 + 1
    assert len([t for t in titles if t.startswith('判断题干')]) == 3
    assert '（共6分，每题2分）' in paper


def test_modify_rule_near_the_500_cap_and_of_a_later_bank(site):
    s, _ = site.login()
    add_bank_questions(site)
    _, exam_id = add_rand_exam(site, s, '修改规则试卷')
    add_rules(site, s, exam_id, [(1, 1, 1000, PDTEST_STYLE, 300)])
    con = site.db()
    range_id = con.execute('SELECT RandExamRangeID FROM RandExamRange WHERE RandExamLogID=?', (exam_id,)).fetchone()[0]
    con.close()
    url = site.url('Admin_RandExamLog_TestAdd.aspx?Action=modi&RandExamRangeID=%d&TKID=1&ExamLogID=%d' % (range_id, exam_id))
    # 改小题量：旧的 300 题不再计入总量，不应被拒为超过 500 题
    r = post_form(s, url, {'tbxTestNum1': '299'}, 'btnOK')
    assert 'Admin_RandExamLog_Test.aspx' in r.url, r.text[:2000]
    assert ranges(site, exam_id) == [(1, 1000, PDTEST_STYLE, 299, 1.0)]
    # 另登记一个排在前面的题库（其科目编号不同）：修改页仍按规则的题库列出科目、章节与题型
    shutil.copy(os.path.join(site.path, 'TKdb', 'YXJC.dll'), os.path.join(site.path, 'TKdb', 'YXJC2.dll'))
    bank = site.db('TKdb/YXJC2.dll')
    bank.execute('UPDATE Subject SET Sbjid=2')
    bank.execute('UPDATE Chapter SET Cptid=2000, Sbjid=2')
    bank.commit()
    bank.close()
    con = site.db()
    con.execute("INSERT INTO TK (TKID, TKName, TKClassID, Sortid, AppEName, Version, DbKind) VALUES (2, '第二题库', 1, 0, 'YXJC2', '', 1)")
    con.commit()
    con.close()
    try:
        con = site.db()
        range_id = con.execute('SELECT RandExamRangeID FROM RandExamRange WHERE RandExamLogID=?', (exam_id,)).fetchone()[0]
        con.close()
        url = site.url('Admin_RandExamLog_TestAdd.aspx?Action=modi&RandExamRangeID=%d&TKID=1&ExamLogID=%d' % (range_id, exam_id))
        page = s.get(url)
        assert page.status_code == 200 and 'value="299"' in page.text, page.text[:2000]
        fields = hidden_fields(page.text)
        assert (fields['ddlTK1'], fields['ddlSubject1'], fields['ddlChapter1'], fields['ddlStyle1']) == ('1', '1', '1000', str(PDTEST_STYLE))
        r = post_form(s, url, {'tbxTestNum1': '2'}, 'btnOK', page=page)
        assert 'Admin_RandExamLog_Test.aspx' in r.url
        assert ranges(site, exam_id) == [(1, 1000, PDTEST_STYLE, 2, 1.0)]
    finally:
        con = site.db()
        con.execute('DELETE FROM TK WHERE TKID=2')
        con.commit()
        con.close()


def test_mandatory_case_group_items_keep_their_own_options(site):
    s, _ = site.login()
    con = site.db('TKdb/YXJC.dll')
    con.execute("INSERT INTO A3Test (A3Testid, FrontTitle) VALUES (1, '甲亢病例')")
    con.execute("INSERT INTO A3TestItem (A3TestID, MainTitle, ItemOrder, A, B, C, D, E, F, G, Answer, ItemNum) "
                "VALUES (1,'第一问',1,'甲','乙','丙','丁','戊','己','庚','G',7)")
    con.execute("INSERT INTO A3TestItem (A3TestID, MainTitle, ItemOrder, A, B, C, D, E, F, G, Answer, ItemNum) "
                "VALUES (1,'第二问',2,'甲','乙','丙','丁','戊','','','A',5)")
    con.execute("INSERT INTO AllTest (TableName, TableID, StyleID, Cptid, Sbjid, SrcID) VALUES ('A3TEST',1,3,1000,1,1)")
    con.commit()
    con.close()
    _, exam_id = add_rand_exam(site, s, '病例组必选题试卷')
    _, drawn = add_mandatory(site, s, exam_id, styleid=3)
    assert drawn
    con = site.db(paper_file(site, exam_id))
    rows = con.execute("SELECT MainTitle, G, ItemNum FROM A3TestItem ORDER BY ItemOrder").fetchall()
    con.close()
    assert rows == [('第一问', '庚', 7), ('第二问', '', 5)]
